// Stand-in for iphlpapi.dll's AddIPAddress / DeleteIPAddress where the OS is not Windows (Linux netlink).
#include <netinet/in.h>
#include <ifaddrs.h>
#include <linux/netlink.h>
#include <linux/rtnetlink.h>
#include <net/if.h>
#include <stdint.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define ERROR_NOT_FOUND 1168

// sends one RTM_NEWADDR / RTM_DELADDR and returns the kernel's answer: 0 or an errno
static uint32_t address_request(int type, int flags, uint32_t address, int prefix, int index)
{
    struct
    {
        struct nlmsghdr nh;
        struct ifaddrmsg ifa;
        char attrs[2 * RTA_SPACE(4)];
    } req;
    memset(&req, 0, sizeof(req));
    req.nh.nlmsg_len = NLMSG_LENGTH(sizeof(req.ifa));
    req.nh.nlmsg_type = type;
    req.nh.nlmsg_flags = NLM_F_REQUEST | NLM_F_ACK | flags;
    req.ifa.ifa_family = AF_INET;
    req.ifa.ifa_prefixlen = prefix;
    req.ifa.ifa_index = index;
    // IFA_LOCAL and IFA_ADDRESS, both the address
    for (int attr = IFA_ADDRESS; attr <= IFA_LOCAL; attr++)
    {
        struct rtattr *rta = (struct rtattr *)((char *)&req + NLMSG_ALIGN(req.nh.nlmsg_len));
        rta->rta_type = attr;
        rta->rta_len = RTA_LENGTH(4);
        memcpy(RTA_DATA(rta), &address, 4);
        req.nh.nlmsg_len = NLMSG_ALIGN(req.nh.nlmsg_len) + RTA_LENGTH(4);
    }

    int fd = socket(AF_NETLINK, SOCK_RAW, NETLINK_ROUTE);
    if (fd < 0)
    {
        return 1;
    }
    struct sockaddr_nl kernel = { .nl_family = AF_NETLINK };
    char answer[512];
    uint32_t result = 1;
    if (sendto(fd, &req, req.nh.nlmsg_len, 0, (struct sockaddr *)&kernel, sizeof(kernel)) >= 0
        && recv(fd, answer, sizeof(answer), 0) >= (ssize_t)NLMSG_LENGTH(sizeof(struct nlmsgerr)))
    {
        struct nlmsghdr *nh = (struct nlmsghdr *)answer;
        if (nh->nlmsg_type == NLMSG_ERROR)
        {
            result = -((struct nlmsgerr *)NLMSG_DATA(nh))->error;
        }
    }
    close(fd);
    return result;
}

// Address and IpMask in network order; the context is the address itself, so that it still names it after a restart
uint32_t AddIPAddress(uint32_t Address, uint32_t IpMask, int IfIndex, uint32_t *NTEContext, uint32_t *NTEInstance)
{
    uint32_t result = address_request(RTM_NEWADDR, NLM_F_CREATE | NLM_F_EXCL, Address, __builtin_popcount(IpMask), IfIndex);
    *NTEContext = result == 0 ? Address : 0;
    *NTEInstance = 0;
    return result;
}

// removes the address from the interface that holds it
uint32_t DeleteIPAddress(uint32_t NTEContext)
{
    struct ifaddrs *list;
    uint32_t result = ERROR_NOT_FOUND;
    if (getifaddrs(&list) != 0)
    {
        return result;
    }
    for (struct ifaddrs *i = list; i != NULL; i = i->ifa_next)
    {
        if (i->ifa_addr != NULL && i->ifa_addr->sa_family == AF_INET
            && ((struct sockaddr_in *)i->ifa_addr)->sin_addr.s_addr == NTEContext)
        {
            int prefix = __builtin_popcount(((struct sockaddr_in *)i->ifa_netmask)->sin_addr.s_addr);
            result = address_request(RTM_DELADDR, 0, NTEContext, prefix, if_nametoindex(i->ifa_name));
            break;
        }
    }
    freeifaddrs(list);
    return result;
}
